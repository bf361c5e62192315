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

-- Definitions.
CREATE TABLE employer (
    id serial PRIMARY KEY,
    company_name text NOT NULL,
    economic_code text NOT NULL,
    address1 text NOT NULL DEFAULT '',
    address2 text NOT NULL DEFAULT '',
    address3 text NOT NULL DEFAULT ''
);

CREATE TABLE supervisor (
    id serial PRIMARY KEY,
    employer_id int NOT NULL REFERENCES employer,
    name text NOT NULL,
    family text NOT NULL,
    mobile text NOT NULL DEFAULT ''
);

-- cost_center and license_code: 0 hidden, 1 optional, 2 mandatory. day_urgency_*: days allowed per urgency N, U, H, E.
CREATE TABLE contract (
    id serial PRIMARY KEY,
    employer_id int NOT NULL REFERENCES employer,
    code text NOT NULL,
    title text NOT NULL,
    amount text NOT NULL DEFAULT '0',
    start_date text,
    endt_date text,
    pre_number text NOT NULL DEFAULT '',
    day_urgency_n smallint NOT NULL DEFAULT 0,
    day_urgency_u smallint NOT NULL DEFAULT 0,
    day_urgency_h smallint NOT NULL DEFAULT 0,
    day_urgency_e smallint NOT NULL DEFAULT 0,
    cost_center int NOT NULL DEFAULT 0,
    license_code int NOT NULL DEFAULT 0
);

-- type: false material, true outsourcing.
CREATE TABLE supply_category (
    id serial PRIMARY KEY,
    name text NOT NULL,
    type boolean NOT NULL
);

CREATE TABLE supply_place (
    id serial PRIMARY KEY,
    name text NOT NULL,
    address text NOT NULL DEFAULT '',
    tel text NOT NULL DEFAULT '',
    fax text NOT NULL DEFAULT '',
    mobile text NOT NULL DEFAULT '',
    economic_code text NOT NULL DEFAULT '',
    operator_name text NOT NULL DEFAULT '',
    quality int NOT NULL DEFAULT 0
);

CREATE TABLE supply_place_category (
    place_id int NOT NULL REFERENCES supply_place,
    category_id int NOT NULL REFERENCES supply_category,
    PRIMARY KEY (place_id, category_id)
);

CREATE TABLE consumer_category (
    id serial PRIMARY KEY,
    name text NOT NULL,
    parent_id int REFERENCES consumer_category
);

CREATE TABLE consumer_item (
    id serial PRIMARY KEY,
    category_id int NOT NULL REFERENCES consumer_category,
    specification text NOT NULL,
    demensions text NOT NULL DEFAULT '',
    price bigint NOT NULL DEFAULT 0,
    buy_date text,
    factor_number int NOT NULL DEFAULT 0,
    user_id int REFERENCES users
);

-- Requests and their work. Statuses and types hold the numbers of the EntityLayer.Definitions enums;
-- prev_status is the status a suspension returns to.
CREATE TABLE request (
    id serial PRIMARY KEY,
    contract_id int NOT NULL REFERENCES contract,
    code int NOT NULL,
    be_returned int NOT NULL DEFAULT 0,
    active boolean NOT NULL DEFAULT true,
    status int NOT NULL DEFAULT 0,
    prev_status int,
    suspension_id int,
    supervisor_id int REFERENCES supervisor,
    transferee_user_id int REFERENCES users,
    user_id int REFERENCES users,
    employer_code text NOT NULL DEFAULT '',
    process_type int NOT NULL DEFAULT 0,
    urgency int NOT NULL DEFAULT 0,
    license_code text NOT NULL DEFAULT '',
    number int NOT NULL DEFAULT 0,
    enter_date text,
    authorized_date text,
    finish_date text,
    status_send_to_employer boolean NOT NULL DEFAULT false,
    description_request text NOT NULL DEFAULT '',
    map_number bigint NOT NULL DEFAULT 0,
    cost_center int NOT NULL DEFAULT 0,
    material_code text NOT NULL DEFAULT '',
    priority_number int NOT NULL DEFAULT 0,
    priority_timing int NOT NULL DEFAULT 0
);

CREATE TABLE planing (
    request_id int PRIMARY KEY REFERENCES request,
    liquity int NOT NULL DEFAULT 0,
    volume int NOT NULL DEFAULT 0,
    priority int NOT NULL DEFAULT 0,
    commitment_date text,
    estimate_amount bigint NOT NULL DEFAULT 0,
    status_analys int NOT NULL DEFAULT 0,
    submit_analis_amount bigint NOT NULL DEFAULT 0,
    submit_analys_date text,
    confirm_analys_amount bigint NOT NULL DEFAULT 0,
    confirm_analys_date text,
    preparer_user_id int REFERENCES users
);

-- Files of a request (request_id set) or of a material or an outsourcing (request_id null).
CREATE TABLE atach_file (
    id serial PRIMARY KEY,
    request_id int REFERENCES request,
    file_name text NOT NULL,
    upload_date text,
    file_group int NOT NULL DEFAULT 0,
    file_data bytea
);

CREATE TABLE request_description (
    id serial PRIMARY KEY,
    request_id int NOT NULL REFERENCES request,
    user_id int REFERENCES users,
    text text NOT NULL,
    date text,
    stage text
);

-- request_id is null for the store's own material.
CREATE TABLE activity (
    id serial PRIMARY KEY,
    request_id int REFERENCES request,
    activity_type int NOT NULL,
    status int NOT NULL DEFAULT 0,
    prev_status int,
    suspension_id int,
    priority int NOT NULL DEFAULT 0,
    require_date text,
    prerequisite_set boolean NOT NULL DEFAULT false,
    applicant_user_id int REFERENCES users
);

CREATE TABLE activity_prerequisite (
    activity_id int NOT NULL REFERENCES activity,
    prerequisite_id int NOT NULL REFERENCES activity,
    PRIMARY KEY (activity_id, prerequisite_id)
);

CREATE TABLE workshop (
    id serial PRIMARY KEY,
    activity_id int NOT NULL UNIQUE REFERENCES activity,
    job_action_id int REFERENCES job,
    executor_id int REFERENCES personel,
    hourly_forecast int NOT NULL DEFAULT 0,
    tool_description text NOT NULL DEFAULT '',
    activity_statment text NOT NULL DEFAULT '',
    priority int NOT NULL DEFAULT 0,
    status int NOT NULL DEFAULT 0
);

CREATE TABLE action_workshop (
    id serial PRIMARY KEY,
    workshop_id int NOT NULL REFERENCES workshop,
    done_date text NOT NULL,
    job_action_id int REFERENCES job,
    executor_id int REFERENCES personel,
    description_done text NOT NULL DEFAULT '',
    hourly_done int NOT NULL DEFAULT 0,
    user_id int REFERENCES users
);

CREATE TABLE material (
    id serial PRIMARY KEY,
    activity_id int NOT NULL REFERENCES activity,
    consumer_item_id int REFERENCES consumer_item,
    technical_description text NOT NULL DEFAULT '',
    number int NOT NULL DEFAULT 0,
    unit text NOT NULL DEFAULT '',
    employer_supply boolean NOT NULL DEFAULT false,
    supply_category_id int REFERENCES supply_category,
    supply_place_id int REFERENCES supply_place,
    picture_id int REFERENCES atach_file,
    status int NOT NULL DEFAULT 1,
    amount bigint NOT NULL DEFAULT 0,
    forecast_amount bigint NOT NULL DEFAULT 0,
    payment_method text,
    issue_remittance_date text,
    confirm_remittance_date text,
    supply_date text,
    total_amount bigint NOT NULL DEFAULT 0,
    transport_amount bigint NOT NULL DEFAULT 0,
    factor_no text,
    cost_location boolean NOT NULL DEFAULT false,
    pay_ok boolean NOT NULL DEFAULT false,
    pay_date text,
    delivery_date text,
    transferee_user_id int REFERENCES users,
    delivery_personel_id int REFERENCES personel,
    description text NOT NULL DEFAULT ''
);

CREATE TABLE buy_service (
    id serial PRIMARY KEY,
    activity_id int NOT NULL UNIQUE REFERENCES activity,
    status int NOT NULL DEFAULT 0,
    technical_description text NOT NULL DEFAULT '',
    no int NOT NULL DEFAULT 0,
    unit text NOT NULL DEFAULT '',
    required_date text,
    aplicant_user_id int REFERENCES users,
    supply_category_id int REFERENCES supply_category,
    supply_place_id int REFERENCES supply_place,
    done_place_id int REFERENCES supply_place,
    picture_id int REFERENCES atach_file,
    forecast_amount bigint NOT NULL DEFAULT 0,
    payment_method text,
    issue_remittance_date text,
    confirm_remittance_date text,
    transport_device int NOT NULL DEFAULT 0,
    transport_device_number text,
    driver_name text,
    driver_tel text,
    send_amount bigint NOT NULL DEFAULT 0,
    contract_date text,
    cost_contract bigint NOT NULL DEFAULT 0,
    no_contract text,
    cost_location boolean NOT NULL DEFAULT false,
    exit_permit_number int NOT NULL DEFAULT 0,
    final_amount bigint NOT NULL DEFAULT 0,
    transferee_user_id int REFERENCES users,
    done_date text,
    delivery_date text,
    description text NOT NULL DEFAULT ''
);

-- The run: working hours per calendar day, and each person's hours per day.
CREATE TABLE calendar (
    id serial PRIMARY KEY,
    date text NOT NULL UNIQUE,
    time smallint NOT NULL DEFAULT 0
);

CREATE TABLE daily_operation (
    id serial PRIMARY KEY,
    personel_id int NOT NULL REFERENCES personel,
    date text NOT NULL,
    defult int NOT NULL DEFAULT 0,
    absent int NOT NULL DEFAULT 0,
    vacation int NOT NULL DEFAULT 0,
    overtime int NOT NULL DEFAULT 0,
    disposal int NOT NULL DEFAULT 0,
    present int NOT NULL DEFAULT 0,
    UNIQUE (personel_id, date)
);

-- The first administrator (type 1, Admin): user name admin, password admin.
INSERT INTO personel (name, family, father) VALUES ('مدیر', 'سیستم', '-');
INSERT INTO users (personel_id, user_name, password, type, profile, nonworkshopdaily, requestshow, contract, receiving, programing,
    preparation, running, buyservice, material, supplyplace, cost, statusreport, transportation, financial, report)
VALUES (1, 'admin', 'admin', 1, true, true, true, true, true, true, true, true, true, true, true, true, true, true, true, true);
