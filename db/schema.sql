-- FenlaTra database. Dates are Persian yyyy/MM/dd text. Run on an empty database.

CREATE TABLE setting (
    id int PRIMARY KEY DEFAULT 1,
    company_name text,
    is_custom_program_date boolean NOT NULL DEFAULT false,
    custom_program_date text,
    manager_job_id int NOT NULL DEFAULT 0,
    prepration_job_id int NOT NULL DEFAULT 0
);

-- Proficiencies (determin_level 0, level 0) and their activities (determin_level 1, level = the proficiency id).
CREATE TABLE job (
    id serial PRIMARY KEY,
    name text NOT NULL,
    detail text,
    level int NOT NULL DEFAULT 0,
    determin_level int NOT NULL DEFAULT 0,
    type boolean NOT NULL DEFAULT true
);

CREATE TABLE personel (
    id serial PRIMARY KEY,
    name text NOT NULL,
    family text NOT NULL,
    father text,
    gender boolean NOT NULL DEFAULT true,
    burth text,
    employment_date text,
    place text,
    grp text,
    last_degree_education text,
    address text,
    meli_code bigint NOT NULL DEFAULT 0,
    tel bigint NOT NULL DEFAULT 0,
    mobile bigint NOT NULL DEFAULT 0,
    salary bigint NOT NULL DEFAULT 0,
    personal_code int NOT NULL DEFAULT 0,
    top_proficiency_id int NOT NULL DEFAULT 0,
    active boolean NOT NULL DEFAULT true
);

CREATE TABLE personel_job (
    personel_id int NOT NULL REFERENCES personel,
    job_id int NOT NULL REFERENCES job,
    PRIMARY KEY (personel_id, job_id)
);

-- type: 0 SystemAdmin, 1 Admin, 2 User, 3 customer, 4 customerRemittance. One column per access flag.
CREATE TABLE users (
    id serial PRIMARY KEY,
    personel_id int NOT NULL UNIQUE REFERENCES personel,
    user_name text NOT NULL UNIQUE,
    password text NOT NULL,
    type int NOT NULL,
    profile boolean NOT NULL DEFAULT false,
    nonworkshopdaily boolean NOT NULL DEFAULT false,
    requestshow boolean NOT NULL DEFAULT false,
    contract boolean NOT NULL DEFAULT false,
    receiving boolean NOT NULL DEFAULT false,
    programing boolean NOT NULL DEFAULT false,
    preparation boolean NOT NULL DEFAULT false,
    running boolean NOT NULL DEFAULT false,
    buyservice boolean NOT NULL DEFAULT false,
    material boolean NOT NULL DEFAULT false,
    supplyplace boolean NOT NULL DEFAULT false,
    cost boolean NOT NULL DEFAULT false,
    statusreport boolean NOT NULL DEFAULT false,
    transportation boolean NOT NULL DEFAULT false,
    financial boolean NOT NULL DEFAULT false,
    report boolean NOT NULL DEFAULT false
);

CREATE TABLE user_log (
    id serial PRIMARY KEY,
    user_id int NOT NULL REFERENCES users,
    computer_name text,
    enter_date text,
    exit_date text
);

-- The first administrator: user name admin, password admin.
INSERT INTO personel (name, family, father) VALUES ('مدیر', 'سیستم', '-');
INSERT INTO users (personel_id, user_name, password, type, profile, nonworkshopdaily, requestshow, contract, receiving, programing,
    preparation, running, buyservice, material, supplyplace, cost, statusreport, transportation, financial, report)
VALUES (1, 'admin', 'admin', 0, true, true, true, true, true, true, true, true, true, true, true, true, true, true, true, true);
